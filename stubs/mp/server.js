// Stand-in of the game's multiplayer server (the socket.io server that MpSocket in src/ServerNET.cs
// talks to). It keeps players and rooms in memory only and computes each reply from what the
// clients sent; nothing is canned. Event names, keys and separators are the game's hidden-string
// ids written as their decimal digits: the game's ResourceLoader.GetCachedString(N) returns N's
// digits on this machine, so e.g. S32044 is the string "32044".
//
// Start: npm ci && node server.js (listens on 127.0.0.1, port MP_PORT, default 5081, namespace /).
// Log, one line per event: "got EVENT PAYLOAD" and "sent EVENT PAYLOAD to TARGET" (payload as JSON,
// target a socket id or a socket.io room name), plus "listening on 127.0.0.1:PORT" at start.
//
// Player states in the roster (S32036): 0 lobby, 1 asked to play, 2 in a match (voting or
// downloading), 3 song files ready, 4 playing. The client copies its own state into its roomState,
// so the state sent must match its local progress (it waits for the start message in state 3).
// Roster status (S22386): "0" while no match runs in the room, "2" while one runs: status 0 makes
// the client reset its lobby (it stops downloads and clears the choices), which would break a match.
'use strict';
const http = require('http');
const crypto = require('crypto');
const { Server } = require('socket.io');

const PORT = Number(process.env.MP_PORT || 5081);
const MAX_PLAYERS = 10;
// The game's bundled songs, which need no download (Multiplayer.cs PrepareSongRoutine): the four choices.
const SONGS = [
  { id: '1', title: 'song1' }, { id: '31', title: 'song31' },
  { id: '53', title: 'song53' }, { id: '10', title: 'song10' },
];
const NO_VOTE = '2400';      // vote sent when the choice countdown ends without a choice
const FIFTH_CHOICE = '19004'; // what the fifth choice button sends (its choice is never set)
// A player ready in the game scene is told to wait for the others only if they are not ready this
// long after it: players that load together start at once, without the game's 40-s wait.
const WAIT_GRACE_MS = Number(process.env.MP_WAIT_GRACE_MS || 2000);

const players = new Map(); // socket id -> { socket, name, uid, gfid, room, slot, state, score, ... }
const rooms = new Map();   // room id -> { id, players: Set of socket ids, match: null | {...} }
let roomCount = 0;
let loginCount = 0;

const httpServer = http.createServer();
// allowEIO3: the game's client generation speaks engine.io revision 3; newer clients speak 4.
const io = new Server(httpServer, { allowEIO3: true });

function log(line) { console.log(line); }
function send(target, event, payload) {
  log(`sent ${event} ${JSON.stringify(payload)} to ${target}`);
  io.to(target).emit(event, payload);
}

// Splits a client string built as SEP0 + v1 + SEP1 + v2 + ... + SEPn: each separator is searched
// from where the previous one ended; the last one must end the string. Returns [v1..vn] or null.
function split(text, seps) {
  if (typeof text !== 'string' || !text.startsWith(seps[0]) || !text.endsWith(seps[seps.length - 1])) return null;
  const end = text.length - seps[seps.length - 1].length;
  const values = [];
  let pos = seps[0].length;
  for (let i = 1; i < seps.length; i++) {
    const at = i === seps.length - 1 ? end : text.indexOf(seps[i], pos);
    if (at < pos) return null;
    values.push(text.slice(pos, at));
    pos = at + seps[i].length;
  }
  return values;
}

function md5(text) { return crypto.createHash('md5').update(text).digest('hex'); }

// ---- rooms, roster and match helpers ----

function roomPlayers(room) { return [...room.players].map((id) => players.get(id)).sort((a, b) => a.slot - b.slot); }
function matchPlayers(room) { return roomPlayers(room).filter((p) => p.inMatch); }
function matchTarget(room) { return room.id + ':match'; }

function sendRoster(room) {
  const list = roomPlayers(room).map((p) => ({
    1657: String(p.slot), 32036: String(p.state), 19397: p.uid, 22088: p.score, 26080: p.name, 1600: '', 1618: '',
  }));
  send(room.id, '32061', { 20498: '22392', 22386: room.match ? '2' : '0', 19248: list });
}

// A system notice in the chat (sender S832, nick = the player): flag S19004 when the player asks to
// play, another flag when it leaves the room (the client picks one of two texts by the flag; what
// they say is hidden); timer S19004 leaves the countdown text alone.
function sendNotice(room, name, flag) {
  send(room.id, '32048', { 19205: '832', 1865: name, 1866: { 19248: '19206', 1860: flag, 1870: '19004' } });
}

// Takes a player out of the match it is in; ends the match when nobody is left in it.
function leaveMatch(p) {
  const room = rooms.get(p.room);
  if (!p.inMatch || !room) return;
  p.inMatch = false;
  p.state = 0;
  p.socket.leave(matchTarget(room));
  const left = matchPlayers(room);
  if (left.length === 0) room.match = null;
  else if (room.match.phase === 'started' && left.length === 1) closeMatch(room, left[0]);
  else { checkVotes(room); checkReady(room); checkStart(room); }
}

// The game scene's "room closed" (status "close", a literal of the game): the player's match is
// over; it goes back to the lobby (or, still waiting to start, wins by default).
function closeMatch(room, p) {
  send(p.socket.id, '32061', { 20498: '22392', 19248: room.id, 22386: 'close' });
  leaveMatch(p);
}

// Takes a player out of its room; the others get the new roster; an empty room is dropped.
function leaveRoom(p) {
  const room = rooms.get(p.room);
  if (!room) return;
  leaveMatch(p);
  room.players.delete(p.socket.id);
  p.socket.leave(room.id);
  p.room = null;
  p.socket.join('lobby');
  if (room.players.size === 0) { rooms.delete(room.id); return; }
  sendNotice(room, p.name, '20705');
  sendRoster(room);
  checkAsks(room);
}

// Ask-to-play rule: as soon as two players of a room with no running match have asked, a match
// starts with every player who asked (later askers wait for the next match).
function checkAsks(room) {
  const askers = roomPlayers(room).filter((p) => p.state === 1);
  if (room.match || askers.length < 2) return;
  room.match = { phase: 'vote', song: null };
  askers.forEach((p, i) => {
    Object.assign(p, { inMatch: true, state: 2, pos: i + 1, vote: null, ready: false, played: null, gameScore: '0' });
    p.socket.join(matchTarget(room));
  });
  send(matchTarget(room), '32044', { 20498: '20503', 19248: '20705', 17664: '19004' });
  const choices = SONGS.map((s, i) => ({ 51: String(i + 1), 26430: s.title, 22222: s.id }));
  send(matchTarget(room), '32044', { 20498: '20503', 19248: '20705', 17664: choices });
  sendRoster(room);
}

// Vote counts per choice (4 songs, then the fifth button, which the client shows while visible).
function sendVotes(room) {
  const counts = [0, 0, 0, 0, 0];
  for (const p of matchPlayers(room)) {
    const i = p.vote === FIFTH_CHOICE ? 4 : SONGS.findIndex((s) => s.id === p.vote);
    if (i >= 0) counts[i]++;
  }
  send(matchTarget(room), '32048', { 19205: '832', 1865: '', 1866: { 19248: '20705', 1883: counts.map(String) } });
  return counts;
}

// When everyone in the match has voted: the most voted song (ties and no votes: earliest choice).
function checkVotes(room) {
  const list = matchPlayers(room);
  if (!room.match || room.match.phase !== 'vote' || list.some((p) => p.vote === null)) return;
  const counts = SONGS.map((s) => list.filter((p) => p.vote === s.id).length);
  const best = counts.indexOf(Math.max(...counts));
  room.match.phase = 'files';
  room.match.song = SONGS[best].id;
  send(matchTarget(room), '32044', { 20498: '20503', 19248: '32682', 20709: '19004', 20722: String(list.length), 17664: room.match.song });
}

// When everyone in the match has its song files: start, and send the game scene its rows.
function checkReady(room) {
  const list = matchPlayers(room);
  if (!room.match || room.match.phase !== 'files' || list.some((p) => !p.ready)) return;
  room.match.phase = 'play';
  list.forEach((p) => { p.state = 4; p.inGame = false; });
  send(matchTarget(room), '32044', { 20498: '20503', 19248: '23624' });
  sendRows(room);
  sendRoster(room);
}

// In the game scene: when every player of the match is ready (S20707), the forced start
// ("playForcedResult", a literal of the game) and the rows; else, after WAIT_GRACE_MS, those ready
// hear how many are ready (S20722) of how many (S20681) ("error" with S19206, literals of the game).
function checkStart(room) {
  const list = matchPlayers(room);
  if (!room.match || room.match.phase !== 'play') return;
  if (list.every((p) => p.inGame)) {
    room.match.phase = 'started';
    send(matchTarget(room), '32044', { 20498: '20503', 19248: 'playForcedResult' });
    sendRows(room);
    return;
  }
  clearTimeout(room.match.waitTimer);
  room.match.waitTimer = setTimeout(() => {
    const ready = list.filter((p) => p.inGame && p.inMatch);
    if (room.match && room.match.phase === 'play' && ready.length < matchPlayers(room).length) {
      ready.forEach((p) => send(p.socket.id, '32044', { 20498: '20503', 19248: 'error', 20709: '19206',
        20722: String(ready.length), 20681: String(matchPlayers(room).length) }));
    }
  }, WAIT_GRACE_MS);
}

// Game-scene rows "socialId;number|...": numbers are positions 1..n in the match (the game scene's
// row arrays are indexed by them), used alike in the S19945 and S22113 messages.
function sendRows(room) {
  send(matchTarget(room), '32055', matchPlayers(room).map((p) => `${p.uid};${p.pos}`).join('|'));
}

// ---- one function per client event ----

// E1 login: "32172"+"32017"+"31848"+NAME+"31869"+UID+"31816"+GFID+"31813"+TOKEN+"31824"+APPID+"32156".
function onLogin(socket, values) {
  const [, name, uid, gfid, token] = values;
  const ok = token === md5('32001' + '20705' + gfid + '32002');
  if (ok && !players.has(socket.id)) {
    players.set(socket.id, { socket, name, uid, gfid, room: null, slot: 0, state: 0, score: '0', chatSlot: (loginCount++ % MAX_PLAYERS) + 1 });
    socket.join('lobby');
  } else if (ok) {
    Object.assign(players.get(socket.id), { name, uid, gfid });
  }
  send(socket.id, '32044', { 20498: '32017', 20515: ok ? '19004' : '20705' });
}

// E2 step: "32172"+"20503"+"31789"+STEP+"31782"+ARG+"31792".
function onStep(p, step, arg) {
  const room = p && rooms.get(p.room);
  if (!room) return;
  if (step === '19206' && p.state === 0) { // ask to play
    p.state = 1;
    sendNotice(room, p.name, '19004');
    sendRoster(room);
    checkAsks(room);
  } else if (step === '20705' && p.inMatch && room.match.phase === 'vote') { // vote (or no vote)
    p.vote = arg === NO_VOTE || arg === FIFTH_CHOICE || SONGS.some((s) => s.id === arg) ? arg : NO_VOTE;
    sendVotes(room);
    checkVotes(room);
  } else if (step === '32682' && p.inMatch && room.match.phase === 'files') { // song files ready
    if (!p.ready) { p.ready = true; p.state = 3; }
    const list = matchPlayers(room);
    send(matchTarget(room), '32044', { 20498: '20503', 19248: '32682', 20709: '19206',
      20722: String(list.filter((q) => q.ready).length), 20681: String(list.length) });
    checkReady(room);
  } else if (step === '20707' && p.inMatch && room.match.phase === 'play') { // ready in the game scene
    p.inGame = true;
    checkStart(room);
  } else if (step === '20614' && p.inMatch && room.match.phase === 'play') { // its wait is over
    matchPlayers(room).filter((q) => !q.inGame).forEach(leaveMatch);
  } else if (step === '19004' && p.inMatch) { // leaves the match (song not loaded, or won)
    leaveMatch(p);
  } else if (step === '21959' && p.inMatch) { // its result countdown is over
    closeMatch(room, p);
  } else if (step === '23624' || step === '2402') { // back in the lobby / download timeout
    leaveMatch(p);
    p.state = 0;
    sendRoster(room);
    checkAsks(room);
  }
}

// E3 leave: exactly "32231". The player leaves its room and is forgotten (the game keeps the
// connection open after leaving, so it must no longer get lobby chat either).
function onLeave(p) {
  if (!p) return;
  leaveRoom(p);
  p.socket.leave('lobby');
  players.delete(p.socket.id);
}

// E4 room: "32172"+CMD+"32164"+DATA+"32180"+UID+"32140"+SCORE+"32132"+TOKEN+"32156".
function onRoom(socket, values) {
  const p = players.get(socket.id);
  if (!p) return;
  const [cmd, data, , score] = values;
  if (cmd === '32222') { // join: pick an open room (the player's own one if it has one)
    let room = rooms.get(p.room) || [...rooms.values()].find((r) => r.players.size < MAX_PLAYERS);
    if (!room) { room = { id: 'room' + ++roomCount, players: new Set(), match: null }; rooms.set(room.id, room); }
    p.joinScore = score || '0';
    send(socket.id, '32061', { 20498: '32203', 20515: '19004', 19248: [room.id] });
  } else if (cmd === '22392') { // enter a room (also sent again when the lobby countdown ends)
    const room = rooms.get(data);
    if (p.room === data) { sendRoster(room); return; }
    if (!room || room.players.size >= MAX_PLAYERS) { // gone or full: the client asks to join again
      send(socket.id, '32061', { 20498: '32192', 20515: '19206' });
      return;
    }
    if (p.room) leaveRoom(p);
    const taken = new Set(roomPlayers(room).map((q) => q.slot));
    p.slot = [...Array(MAX_PLAYERS).keys()].map((i) => i + 1).find((s) => !taken.has(s));
    Object.assign(p, { room: room.id, state: 0, inMatch: false, score: p.joinScore || '0' });
    room.players.add(socket.id);
    socket.leave('lobby');
    socket.join(room.id);
    sendRoster(room);
  }
}

// E5 chat: raw text. In a room it goes to everyone in the room (sender included) with the
// sender's slot. A logged-in player in no room chats with every logged-in player in no room
// (socket.io room "lobby", sender included), under a number 1..10 given at login.
function onChat(socket, text) {
  const p = players.get(socket.id);
  if (!p) return;
  const payload = { 19205: String(p.room ? p.slot : p.chatSlot), 1865: p.name, 1866: text == null ? '' : String(text) };
  send(p.room || 'lobby', '32048', payload);
}

// E6 ping: "19206"; the client only needs some answer on S32036.
function onPing(socket) {
  send(socket.id, '32036', '19206');
}

// E7 play (game scene): the current score. The room's match gets "number;score|...", each time
// after the rows message, since a client that loads the game scene later missed the first one
// (the game scene keeps only the first rows message it gets).
function onPlay(p, score) {
  const room = p && rooms.get(p.room);
  if (!room || !p.inMatch) return;
  p.gameScore = String(parseInt(score, 10) || 0);
  sendRows(room);
  send(matchTarget(room), '19945', matchPlayers(room).map((q) => `${q.pos};${q.gameScore}`).join('|'));
}

// E8 played (game scene): "31797"+SCORE+"31756"+LANES+"31751"+PERCENT+"31792". The match gets
// one "number;score;;;socialId;rank" line per player who has finished, ranks by latest score.
function onPlayed(p, values) {
  const room = p && rooms.get(p.room);
  if (!room || !p.inMatch) return;
  p.gameScore = p.played = String(parseInt(values[0], 10) || 0);
  const list = matchPlayers(room);
  for (const q of list.filter((x) => x.played !== null)) {
    const rank = 1 + list.filter((x) => Number(x.gameScore) > Number(q.gameScore)).length;
    send(matchTarget(room), '22113', `${q.pos};${q.played};;;${q.uid};${rank}`);
  }
}

// ---- wiring ----

io.on('connection', (socket) => {
  log(`connected ${socket.id}`);
  socket.onAny((event, payload) => log(`got ${event} ${JSON.stringify(payload)}`));
  socket.on('32044', (text) => {
    const p = players.get(socket.id);
    if (text === '32231') return onLeave(p);
    const login = split(text, ['32172', '31848', '31869', '31816', '31813', '31824', '32156']);
    if (login && login[0] === '32017') return onLogin(socket, login);
    const step = split(text, ['32172', '31789', '31782', '31792']);
    if (step && step[0] === '20503') return onStep(p, step[1], step[2]);
    log(`not understood on 32044: ${JSON.stringify(text)}`);
  });
  socket.on('32061', (text) => {
    const values = split(text, ['32172', '32164', '32180', '32140', '32132', '32156']);
    if (values) onRoom(socket, values);
    else log(`not understood on 32061: ${JSON.stringify(text)}`);
  });
  socket.on('32048', (text) => onChat(socket, text));
  socket.on('32036', () => onPing(socket));
  socket.on('19945', (score) => onPlay(players.get(socket.id), String(score)));
  socket.on('22113', (text) => {
    const values = split(text, ['31797', '31756', '31751', '31792']);
    if (values) onPlayed(players.get(socket.id), values);
  });
  socket.on('disconnect', (reason) => {
    log(`disconnected ${socket.id} ${reason}`);
    const p = players.get(socket.id);
    if (p) leaveRoom(p);
    players.delete(socket.id);
  });
});

httpServer.listen(PORT, '127.0.0.1', () => log(`listening on 127.0.0.1:${PORT}`));
